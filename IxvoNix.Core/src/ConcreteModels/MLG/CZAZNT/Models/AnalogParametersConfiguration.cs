/*
 * Holds the bay's measurement settings as plain fields, each exposed by a property whose setter
 * passes through SetProperty of ObservableModel, so a read returns the field and no property
 * depends on another. Nothing here checks ranges or ties a Check flag to its threshold, so any
 * value, including a zero or negative float, is stored as given.
 */
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Enums;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models
{
    /// <summary>
    /// Measurement settings of the bay: network frequency, base quantities and the thresholds of
    /// the breaker wear counters, each counter checked only when its flag is set.
    /// </summary>
    public class AnalogParametersConfiguration : ObservableModel
    {
        /// <summary>
        /// FIFTY is the frequency of a newly created configuration; every other field starts at
        /// false or 0 until it is set.
        /// </summary>
        private FREQUENCY frequency = FREQUENCY.FIFTY;
        private bool checkDeviceWorkSpan;
        private bool checkPKWCounter;
        private bool checkSpanWithoutConnectorOperations;
        private bool checkOnOffOperationsCounters;
        /// <summary>
        /// The base and blockade quantities are plain floats with no unit conversion or rounding in
        /// this class.
        /// </summary>
        private float baseCurrent;
        private float characteristicAngle;
        private float blockadeMagnetCurrent;
        private float blkBlockadeVoltage;
        /// <summary>
        /// The four thresholds pair by name with the four Check flags above, but their setters are
        /// independent, so clearing a flag leaves its threshold unchanged.
        /// </summary>
        private float pkwCounterThreshold;
        private float deviceWorkSpanThreshold;
        private float onOffOperationsCounterThreshold;
        private float spanWithoutConnectorOperationsThreshold;

        public FREQUENCY Frequency
        {
            get => frequency;
            set => SetProperty(ref frequency, value);
        }

        public bool CheckDeviceWorkSpan
        {
            get => checkDeviceWorkSpan;
            set => SetProperty(ref checkDeviceWorkSpan, value);
        }

        public bool CheckPKWCounter
        {
            get => checkPKWCounter;
            set => SetProperty(ref checkPKWCounter, value);
        }

        public bool CheckSpanWithoutConnectorOperations
        {
            get => checkSpanWithoutConnectorOperations;
            set => SetProperty(ref checkSpanWithoutConnectorOperations, value);
        }

        public bool CheckOnOffOperationsCounters
        {
            get => checkOnOffOperationsCounters;
            set => SetProperty(ref checkOnOffOperationsCounters, value);
        }

        public float BaseCurrent
        {
            get => baseCurrent;
            set => SetProperty(ref baseCurrent, value);
        }

        public float CharacteristicAngle
        {
            get => characteristicAngle;
            set => SetProperty(ref characteristicAngle, value);
        }

        public float BlockadeMagnetCurrent
        {
            get => blockadeMagnetCurrent;
            set => SetProperty(ref blockadeMagnetCurrent, value);
        }

        public float BLKBlockadeVoltage
        {
            get => blkBlockadeVoltage;
            set => SetProperty(ref blkBlockadeVoltage, value);
        }

        public float PKWCounterThreshold
        {
            get => pkwCounterThreshold;
            set => SetProperty(ref pkwCounterThreshold, value);
        }

        public float DeviceWorkSpanThreshold
        {
            get => deviceWorkSpanThreshold;
            set => SetProperty(ref deviceWorkSpanThreshold, value);
        }

        public float OnOffOperationsCounterThreshold
        {
            get => onOffOperationsCounterThreshold;
            set => SetProperty(ref onOffOperationsCounterThreshold, value);
        }

        public float SpanWithoutConnectorOperationsThreshold
        {
            get => spanWithoutConnectorOperationsThreshold;
            set => SetProperty(ref spanWithoutConnectorOperationsThreshold, value);
        }
    }
}
