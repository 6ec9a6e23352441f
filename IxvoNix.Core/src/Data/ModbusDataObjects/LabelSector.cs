/*
 * Register block carrying a numeric Code; the count goes straight to the base, which keeps it as
 * one read-write address pair.
 */
using IxvoNix.Connect.Protocols.ModbusProtocol;

namespace IxvoNix.Core.Data.ModbusDataObjects
{
    public class LabelSector : MemorySector
    {
        public ushort Code { get; }

        public LabelSector(ushort startAddress, ushort rRegisters, ushort code, string header = "")
            : base(startAddress, rRegisters, header,
                  ModbusAccess.ReadWriteRegister)
        {
            Code = code;
        }
    }
}
