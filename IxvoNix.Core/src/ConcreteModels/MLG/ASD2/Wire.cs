/*
 * Holds one wire's header, warning and alarm thresholds, delay time and coil value; the Translate
 * methods of ASD2_MLG fill these from device pages and write them back.
 */
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace IxvoNix.Core.ConcreteModels.MLG.ASD2
{
    public class Wire : ObservableModel
    {
        #region Fields

        private string header;
        /// <summary>
        /// These are stored as int, yet ASD2_MLG keeps each in one page byte, so only 0 to 255
        /// round-trips.
        /// </summary>
        private int warningThreshold;
        private int alarmThreshold;
        private int delayTime;
        /// <summary>
        /// Sixteen bits, written to the pages as two bytes with the high byte first.
        /// </summary>
        private short coilValue;

        #endregion

        #region Properties

        public string Header { get { return header; } set { SetProperty(ref header, value); } }
        public int WarningThreshold { get { return warningThreshold; } set { SetProperty(ref warningThreshold, value); } }
        public int AlarmThreshold { get { return alarmThreshold; } set { SetProperty(ref alarmThreshold, value); } }
        public int DelayTime { get { return delayTime; } set { SetProperty(ref delayTime, value); } }
        public short CoilValue { get { return coilValue; } set { SetProperty(ref coilValue, value); } }

        #endregion

        #region Constructors

        public Wire(string header)
        {
            Header = header;
        }

        #endregion
    }
}
