using IxvoNix.Core.Data.ModbusDataObjects;

namespace IxvoNix.Core.DataIO.Requests.Modbus
{
    /// <summary>
    /// One sector to write: the target sector, the bytes for it (two per register) and the index of
    /// the basis record where the sector's data begins, so the basis can be updated after the write.
    /// </summary>
    public class ModbusWriteRequest
    {
        public MemorySector Sector { get; }
        public byte[] Data { get; }
        public int SourceIndex { get; }

        public ModbusWriteRequest(MemorySector sector, byte[] data, int sourceIndex = 0)
        {
            Sector = sector;
            Data = data;
            SourceIndex = sourceIndex;
        }
    }
}
