using IxvoNix.Connect.Protocols.ModbusProtocol;

namespace IxvoNix.Core.Data.ModbusDataObjects
{
    /// <summary>
    /// Sektor danych w przestrzeni Coils lub Discrete Inputs w standardzie Modbus
    /// </summary>
    public class BitSector : MemorySector
    {
        /// <summary>
        /// The end address is inclusive. For example, 0 and 99 give 100 bits, read in four requests
        /// of 32, 32, 32 and 4. Either the coil or the discrete input read function is accepted.
        /// </summary>
        public BitSector(ushort startAddrres, ushort endAddress) : base(startAddrres, endAddress, ModbusAccess.CoilStatus,
                                                                      ModbusAccess.InputStatus)
        {
        }
    }
}
