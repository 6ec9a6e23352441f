using IxvoNix.Connect.Protocols.ModbusProtocol;

namespace IxvoNix.Core.Data.ModbusDataObjects
{
    /// <summary>
    /// Sektor danych w przestrzeni Coils lub Discrete Inputs w standardzie Modbus
    /// </summary>
    public class BitSector : MemorySector
    {
        /// <summary>
        /// The end address is inclusive. For example, 0 and 99 give 100 bits, addressed in four blocks
        /// of 32, 32, 32 and 4. Coils are written one at a time with the single-coil function.
        /// </summary>
        public BitSector(ushort startAddrres, ushort endAddress) : base(startAddrres, endAddress, ModbusAccess.WriteSingleCoil)
        {
        }
    }
}
