/*
 * Describes a register block tied to one device function. It passes its address and register count
 * to the MemorySector constructor that takes a count directly, with read-write register access. It
 * keeps the identifying indices, the read-only and set-support flags and the structure index for
 * later lookup.
 */
using IxvoNix.Connect.Protocols.ModbusProtocol;
using IxvoNix.Core.Interfaces;
using System;

namespace IxvoNix.Core.Data.ModbusDataObjects
{
    public class FunctionSector : MemorySector, IStructureIndex
    {
        public ushort Identificator { get; }
        public ushort ModuleIndex { get; }
        public ushort FunctionIndex { get; }
        public ushort ControlIndex { get; }
        public bool ReadOnly { get; }
        public bool SupportsSets { get; }
        public int StructureIndex { get; }

        /// <param name="ident">Numer identyfikacyjny funkcji</param>
        /// <param name="mIndex">Index modułu</param>
        /// <param name="fIndex">Index funkcji</param>
        /// <param name="cIndex">Index konfiguracji</param>
        public FunctionSector(ushort startAddress, ushort rRegisters, ushort ident, ushort mIndex, ushort fIndex, ushort cIndex,
                              string header = "Function sector", bool readOnly = false, bool supportsSets = false,
                              int structureIndex = 0)
            : base(startAddress, rRegisters, header, ModbusAccess.ReadWriteRegister)
        {
            // rRegisters is a count, not an end address, so the base keeps one address pair for
            // the whole block instead of splitting it into 32-register pieces.
            Identificator = ident;
            ModuleIndex = mIndex;
            FunctionIndex = fIndex;
            ControlIndex = cIndex;
            ReadOnly = readOnly;
            SupportsSets = supportsSets;
            StructureIndex = structureIndex;
        }
    }
}
