/*
 * Holds one generator's settings: an on/off flag and three ushort timing values, each limited to 0
 * to 65535. Each of these is set through SetProperty, and a header is fixed when the object is
 * built.
 */
namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models
{
    public class GeneratorConfiguration : ObservableModel
    {
        private bool enabled;
        private ushort period;
        private ushort offset;
        private ushort fill;
        public bool Enabled
        {
            get => enabled;
            set => SetProperty(ref enabled, value);
        }

        public ushort Period
        {
            get => period;
            set => SetProperty(ref period, value);
        }

        public ushort Offset
        {
            get => offset;
            set => SetProperty(ref offset, value);
        }

        public ushort Fill
        {
            get => fill;
            set => SetProperty(ref fill, value);
        }

        /// <summary>
        /// A plain auto-property, so unlike the other four values its setter does not go through
        /// SetProperty.
        /// </summary>
        public string Header { get; set; }

        /// <summary>
        /// Only the header is set. Enabled starts false, and Period, Offset and Fill start at 0.
        /// </summary>
        public GeneratorConfiguration(string header)
        {
            Header = header;
        }
    }
}
