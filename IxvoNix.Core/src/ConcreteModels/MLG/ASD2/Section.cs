/*
 * Holds one section's voltage thresholds, their delays and its wires. ASD2_MLG creates two of
 * these in Initialize, fills them from raw pages in Translate and writes them back in the reverse
 * Translate. Every property setter goes through SetProperty, inherited from ObservableModel.
 */
using System;
using System.Linq;

namespace IxvoNix.Core.ConcreteModels.MLG.ASD2
{
    /// <summary>
    /// One monitored section: voltage warning and alarm thresholds with their delays, plus 32
    /// wires. Each value is stored in a single byte, so values outside 0 to 255 are truncated on
    /// write.
    /// </summary>
    public class Section : ObservableModel
    {
        #region Fields

        /// <summary>
        /// Display text only, such as "Sekcja 1". The page translation in ASD2_MLG never reads or
        /// writes it.
        /// </summary>
        private string header;
        /// <summary>
        /// ASD2_MLG passes itself here when it builds its sections.
        /// </summary>
        private ConfigurationObject parent;
        /// <summary>
        /// The eight voltage values share page 46. The first section takes bytes 1 to 8 and the
        /// second takes bytes 9 to 15. The second section's DelayAlarmVoltageOverThreshold does not
        /// fit there and goes to page 47, byte 1.
        /// </summary>
        private int warningVoltageUnderThreshold;
        private int warningVoltageOverThreshold;
        private int delayWarningVoltageUnderThreshold;
        private int delayWarningVoltageOverThreshold;
        private int alarmVoltageUnderThreshold;
        private int alarmVoltageOverThreshold;
        private int delayAlarmVoltageUnderThreshold;
        private int delayAlarmVoltageOverThreshold;
        /// <summary>
        /// ASD2_MLG indexes Wires[i % 32] for i up to 63. An array shorter than 32 would make
        /// Translate throw.
        /// </summary>
        private Wire[] wires;

        #endregion

        #region Properties

        public string Header { get { return header; } set { SetProperty(ref header, value); } }
        public ConfigurationObject Parent { get { return parent; } set { SetProperty(ref parent, value); } }
        public int WarningVoltageUnderThreshold { get { return warningVoltageUnderThreshold; } set { SetProperty(ref warningVoltageUnderThreshold, value); } }
        public int WarningVoltageOverThreshold { get { return warningVoltageOverThreshold; } set { SetProperty(ref warningVoltageOverThreshold, value); } }
        public int DelayWarningVoltageUnderThreshold { get { return delayWarningVoltageUnderThreshold; } set { SetProperty(ref delayWarningVoltageUnderThreshold, value); } }
        public int DelayWarningVoltageOverThreshold { get { return delayWarningVoltageOverThreshold; } set { SetProperty(ref delayWarningVoltageOverThreshold, value); } }
        public int AlarmVoltageUnderThreshold { get { return alarmVoltageUnderThreshold; } set { SetProperty(ref alarmVoltageUnderThreshold, value); } }
        public int AlarmVoltageOverThreshold { get { return alarmVoltageOverThreshold; } set { SetProperty(ref alarmVoltageOverThreshold, value); } }
        public int DelayAlarmVoltageUnderThreshold { get { return delayAlarmVoltageUnderThreshold; } set { SetProperty(ref delayAlarmVoltageUnderThreshold, value); } }
        public int DelayAlarmVoltageOverThreshold { get { return delayAlarmVoltageOverThreshold; } set { SetProperty(ref delayAlarmVoltageOverThreshold, value); } }

        public Wire[] Wires { get { return wires; } set { SetProperty(ref wires, value); } }

        #endregion

        #region Constructors

        /// <summary>
        /// The parent comes first and the header second, which is the reverse of ASD2_MLG's own
        /// constructor order.
        /// </summary>
        public Section(ConfigurationObject parent, string _header)
        {
            Parent = parent;
            Header = _header;

            // Exactly 32 wires, numbered from 1 in the header. ASD2_MLG maps wire index i % 32
            // into this array.
            Wires = Enumerable.Range(1, 32).Select(i => new Wire(string.Format("Przewód {0}", i))).ToArray();
        }

        #endregion
    }
}
