/*
 * A function sector fixed as writable and supporting sets; only its default header differs, and
 * the remaining arguments pass through unchanged.
 */
namespace IxvoNix.Core.Data.ModbusDataObjects
{
    public class SafetyModuleConfigSector : FunctionSector
    {
        public SafetyModuleConfigSector(ushort startAddress, ushort rRegisters, ushort ident, ushort mIndex, ushort fIndex, ushort cIndex,
                                        string header = "SafetyModuleSector", int structureIndex = 0) 
            :base(startAddress, rRegisters, ident, mIndex, fIndex, cIndex, header, false, true, structureIndex)
        {
        }
    }
}
