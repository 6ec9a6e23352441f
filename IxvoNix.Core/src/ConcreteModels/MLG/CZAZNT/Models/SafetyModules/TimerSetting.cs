/*
 * Holds one timer entry. Header and Index are fixed at construction, while Enabled and Value
 * assign through SetProperty. Minimum, Maximum and Format are plain properties that this class
 * never applies to Value.
 */
namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules
{
    public class TimerSetting : ObservableModel
    {
        public string Header { get; }

        private bool enabled;
        public bool Enabled
        {
            get => enabled;
            set => SetProperty(ref enabled, value);
        }

        public int Index { get; }

        private ushort _value;
        public ushort Value
        {
            get => _value;
            set => SetProperty(ref _value, value);
        }

        public ushort Minimum { get; set; }

        public ushort Maximum { get; set; }

        public string Format { get; set; }

        public TimerSetting(string header, int index)
        {
            Header = header;
            Enabled = false;
            Index = index;
        }

        /// <summary>
        /// Index keeps its default of 0 with this constructor.
        /// </summary>
        public TimerSetting(string header)
        {
            Header = header;
            Enabled = false;
        }
    }
}
