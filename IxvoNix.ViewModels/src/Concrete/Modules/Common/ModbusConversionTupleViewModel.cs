/*
 * Wraps a ModbusConversionTuple model for binding and adds two short values, Value and
 * IECDividedValue, that raise change notification through SetProperty and read -1 until first
 * assigned.
 */
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.ViewModels.Base;

namespace IxvoNix.ViewModels.Concrete.Modules.Common
{
    public class ModbusConversionTupleViewModel : ViewModelBase
    {
        public ModbusConversionTuple Represented { get; }

        public short Value
        {
            get { return val; }
            set { SetProperty(ref val, value); }
        }
        /// <summary>
        /// Starts at -1, so bindings show -1 until the setter first runs.
        /// </summary>
        private short val = -1;

        public short IECDividedValue
        {
            get { return iecDividedValue; }
            set { SetProperty(ref iecDividedValue, value); }
        }
        private short iecDividedValue = -1;

        public ModbusConversionTupleViewModel(ModbusConversionTuple represented)
        {
            Represented = represented;
        }
    }
}
