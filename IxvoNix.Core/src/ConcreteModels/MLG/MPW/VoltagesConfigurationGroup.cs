/*
 * Holds one supply group's header and eight byte-sized voltage settings, which the MPW_MLG
 * Translate methods copy to and from the device frames.
 */
using Common.Library;
using Common.Library.Attributes;

namespace IxvoNix.Core.ConcreteModels.MLG.MPW
{
    /// <summary>
    /// Four voltage thresholds and four times for one supply group; each value fits in one device
    /// byte.
    /// </summary>
    public class VoltagesConfigurationGroup : ObservableModel
    {
        private string header;
        /// <summary>
        /// In a frame the four thresholds come first (overvoltage AL, overvoltage UP, undervoltage
        /// UP, undervoltage AL), then the four times in that order; the order of these fields plays
        /// no part.
        /// </summary>
        private byte overvoltageALThreshold;
        private byte overvoltageALTime;
        private byte overvoltageUPThreshold;
        private byte overvoltageUPTime;
        private byte undervoltageUPThreshold;
        private byte undervoltageUPTime;
        private byte undervoltageALThreshold;
        private byte undervoltageALTime;

        /// <summary>
        /// The header is not written to the frames.
        /// </summary>
        public string Header { get => header; set => SetProperty(ref header, value); }
        public byte OvervoltageALThreshold { get => overvoltageALThreshold; set => SetProperty(ref overvoltageALThreshold, value); }
        public byte OvervoltageALTime { get => overvoltageALTime; set => SetProperty(ref overvoltageALTime, value); }
        public byte OvervoltageUPThreshold { get => overvoltageUPThreshold; set => SetProperty(ref overvoltageUPThreshold, value); }
        public byte OvervoltageUPTime { get => overvoltageUPTime; set => SetProperty(ref overvoltageUPTime, value); }
        public byte UndervoltageUPThreshold { get => undervoltageUPThreshold; set => SetProperty(ref undervoltageUPThreshold, value); }
        public byte UndervoltageUPTime { get => undervoltageUPTime; set => SetProperty(ref undervoltageUPTime, value); }
        public byte UndervoltageALThreshold { get => undervoltageALThreshold; set => SetProperty(ref undervoltageALThreshold, value); }
        /// <summary>
        /// For an odd group this byte goes to byte 1 of the next frame; group 1 uses frame 49.
        /// </summary>
        public byte UndervoltageALTime { get => undervoltageALTime; set => SetProperty(ref undervoltageALTime, value); }

        /// <summary>
        /// Every group is created with a header, as MPW_MLG.Initialize does for its four.
        /// </summary>
        public VoltagesConfigurationGroup(string header)
        {
            Header = header;
        }
    }
}
