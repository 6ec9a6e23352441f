/*
 * Builds a fixed table of Modbus conversion entries: fourteen static-state entries followed by
 * fourteen measurement entries. Each kind carries its own function code.
 */
using IxvoNix.Core.ConcreteModels.Enums;
using System.Linq;

namespace IxvoNix.Core.ConcreteModels.MLG
{
    public class ModbusConverterConfiguration : ObservableModel
    {
        private const int FUN_STATIC_STATES = 51;

        private const int FUN_MEASUREMENTS = 50;

        /// <summary>
        /// Each kind gets this many entries, with Inf running from 1 to 14.
        /// </summary>
        private const int NUMBER_OF_POINTS = 14;

        private byte numberOfStaticStates;

        private byte numberOfMeasurements;

        public byte NumberOfStaticStates
        {
            get
            {
                return numberOfStaticStates;
            }

            set
            {
                SetProperty(ref numberOfStaticStates, value);
            }
        }

        public byte NumberOfMeasurements
        {
            get
            {
                return numberOfMeasurements;
            }

            set
            {
                SetProperty(ref numberOfMeasurements, value);
            }
        }

        public ModbusConversionTuple[] Targets { get; }

        public ModbusConverterConfiguration()
        {
            // Range(1, 14) gives Inf values 1 through 14, all with function 51 and type Static.
            var staticStateConverters = Enumerable.Range(1, NUMBER_OF_POINTS).Select(i => new ModbusConversionTuple(FUN_STATIC_STATES, i, ModbusConversionType.Static));
            var measuremntConverters = Enumerable.Range(1, NUMBER_OF_POINTS).Select(i => new ModbusConversionTuple(FUN_MEASUREMENTS, i, ModbusConversionType.Measurement));

            // ToArray creates the 28 objects once, so Targets holds indices 0-13 for static
            // entries and 14-27 for measurements. The two count properties are not linked to this
            // array.
            Targets = staticStateConverters.Concat(measuremntConverters).ToArray();
        }
    }
}
