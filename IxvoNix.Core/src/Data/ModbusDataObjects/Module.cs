/*
 * Plain mutable record: four one-byte values for identifier, module, function and control index,
 * plus an int register count, all set by the constructor and changeable later.
 */
namespace IxvoNix.Core.Data.ModbusDataObjects
{
    public class Module
    {
        public byte Identificator { get; set; }
        public byte ModuleIndex { get; set; }
        public byte FunctionIndex { get; set; }
        public byte ControlIndex { get; set; }
        public int RegistersCount { get; set; }

        public Module(byte _ident, byte _mIndex, byte _fIndex, byte _cIndex, int _rRegisters)
        {
            Identificator = _ident;
            ModuleIndex = _mIndex;
            FunctionIndex = _fIndex;
            ControlIndex = _cIndex;
            RegistersCount = _rRegisters;
        }
    }
}
